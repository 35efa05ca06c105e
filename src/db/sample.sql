-- Sample data for the example program: a department, a doctor, a room with two screens and three
-- waiting patients. Load it after schema.sql.

insert into department (departmentid, departmentname, departmentnameen) values ('D01', '内科', 'Internal Medicine');
insert into doctor (doctorid, departmentid, doctorname, doctornameen, doctortitle, doctortitleen, doctorintroduction)
    values ('DOC01', 'D01', '张医生', 'Dr Zhang', '主任医师', 'Chief Physician', '擅长内科常见病');
insert into room (roomid, roomname, roomnameen, roomintroduction, ledroomno) values ('R01', '一诊室', 'Room 1', '内科诊室', '01');
insert into terminal (deviceid, devicecode, roomid, departmentid) values ('DEV01', '1', 'R01', 'D01'), ('DEV02', '2', 'R01', 'D01');
insert into queue (serialnumber, departmentid, roomid, callroomid, doctorid, calldoctorid, doctorname, patiinfoname, printqueueno, rsrctypeid, queueordertype, stateid)
    values ('S0001', 'D01', 'R01', 'R01', 'DOC01', 'DOC01', '张医生', '王小明', 'A001', '普通', 'A', 0),
           ('S0002', 'D01', 'R01', 'R01', 'DOC01', 'DOC01', '张医生', '李四', 'A002', '普通', 'A', 0),
           ('S0003', 'D01', 'R01', 'R01', 'DOC01', 'DOC01', '张医生', '周五', 'A003', '普通', 'A', 0);
